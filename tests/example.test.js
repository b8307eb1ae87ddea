const { test, before, beforeEach, after } = require('node:test');
const assert = require('node:assert');
const { spawn } = require('node:child_process');
const { chromium } = require('playwright-core');

const url = 'http://127.0.0.1:5123/';
let server, browser, page, calls;

async function call(name, text = '') {
  await page.fill('#text', text);
  await page.click(`button:text-is("${name}")`);
  await page.waitForFunction(calls => out.dataset.calls == calls, ++calls);
  return page.textContent('#out');
}

before(async () => {
  server = spawn('dotnet', ['run', '--no-build', '--project', 'example', '--urls', url], { detached: true });
  while (!await fetch(url).catch(() => null)) await new Promise(resolve => setTimeout(resolve, 300));
  browser = await chromium.launch({ executablePath: '/usr/bin/chromium', args: ['--no-sandbox'] });
});

beforeEach(async () => {
  page = await browser.newPage();
  calls = 0;
  await page.goto(url);
  await page.waitForFunction(() => document.body.innerHTML.includes('<!--!-->'));
});

after(() => {
  browser.close();
  process.kill(-server.pid);
});

test('J2 ids and classes', async () => {
  await call('AddIdByClase', 'item first');
  await call('SetClassBySelector', '#first big');
  await call('RemoveAllOcurrencesSelectorID', 'li');
  assert.equal(await page.innerHTML('ul'), '<li class="big">One</li><li class="item">Two</li>');
});

test('J3 queries', async () => {
  assert.equal(await call('CountElementExistToHTML', '.item'), '2');
  assert.equal(await call('GetWidthBySelector', '.box'), '120');
  assert.equal(await call('GetHeightBySelector', '.none'), '0');
  await call('FocusElement', '#target');
  assert.ok(await page.$('#target:focus'));
});

test('J4 references', async () => {
  await call('EnableNavButton', 'false');
  assert.ok(await page.isDisabled('#nav'));
  await call('EnableNavButton', 'true');
  assert.ok(await page.isEnabled('#nav'));
  await call('SetInputValue', 'typed');
  assert.equal(await page.inputValue('#target'), 'typed');
});

test('J5 combo boxes', async () => {
  await call('ParentComboBox', '#father #child');
  assert.equal(await page.textContent('#child'), 'A1');
  await page.selectOption('#father', 'b');
  assert.equal(await page.textContent('#child'), 'B1');
});
