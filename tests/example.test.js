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

async function drag(selector, dx, dy = 0) {
  const { x, y, width, height } = await page.locator(selector).boundingBox();
  await page.mouse.move(x + width - 2, y + height - 5);
  await page.mouse.down();
  await page.mouse.move(x + width - 2 + dx, y + height - 5 + dy);
  await page.mouse.up();
}

before(async () => {
  server = spawn('dotnet', ['run', '--no-build', '--project', 'example', '--urls', url], { detached: true });
  while (!await fetch(url).catch(() => null)) await new Promise(resolve => setTimeout(resolve, 300));
  browser = await chromium.launch({ executablePath: '/usr/bin/chromium', args: ['--no-sandbox'] });
});

beforeEach(async () => {
  page = await browser.newPage({ permissions: ['clipboard-read', 'clipboard-write'] });
  calls = 0;
  await page.goto(url);
  await page.waitForSelector('.ql-editor');
});

after(() => {
  browser.close();
  process.kill(-server.pid);
});

test('ids and classes', async () => {
  await call('AddIdByClase', 'item first');
  await call('SetClassBySelector', '#first big');
  await call('RemoveAllOcurrencesSelectorID', 'li');
  assert.equal(await page.innerHTML('ul'), '<li class="big">One</li><li class="item">Two</li>');
});

test('queries', async () => {
  assert.equal(await call('CountElementExistToHTML', '.item'), '2');
  assert.equal(await call('GetWidthBySelector', '.box'), '120');
  assert.equal(await call('GetHeightBySelector', '.none'), '0');
  await call('FocusElement', '#target');
  assert.ok(await page.$('#target:focus'));
});

test('references', async () => {
  await call('EnableNavButton', 'false');
  assert.ok(await page.isDisabled('#nav'));
  await call('EnableNavButton', 'true');
  assert.ok(await page.isEnabled('#nav'));
  await call('SetInputValue', 'typed');
  assert.equal(await page.inputValue('#target'), 'typed');
});

test('combo boxes', async () => {
  await call('ParentComboBox', '#father #child');
  assert.equal(await page.textContent('#child'), 'A1');
  await page.selectOption('#father', 'b');
  assert.equal(await page.textContent('#child'), 'B1');
});

test('paste', async () => {
  const paste = file => page.evaluate(file => {
    const data = new DataTransfer();
    file ? data.items.add(new File(['x'], file)) : data.setData('text/plain', 'x');
    drop.dispatchEvent(new ClipboardEvent('paste', { clipboardData: data }));
    return document.querySelector('[type=file]').files.length;
  }, file);
  await paste('pasted.txt');
  await page.waitForSelector('#out:text-is("pasted.txt")');
  assert.equal(await paste(), 1);
});

test('drag', async () => {
  const translates = () => page.$$eval('.modal, .confirm', boxes => boxes.map(box => box.style.translate));
  await call('DragAndDropModal', 'modal');
  await drag('.modal', 50);
  await drag('.modal h3', 40, -20);
  await call('DragAndDropConfirm', 'confirm');
  await drag('.confirm', 30);
  assert.deepEqual(await translates(), ['40px -20px', '30px']);
  await call('RestoreTranslateByClassName', 'modal');
  assert.deepEqual(await translates(), ['', '30px']);
});

test('resize', async () => {
  await call('Resizable', 'box');
  assert.equal(await page.$eval('.box', box => getComputedStyle(box).resize), 'both');
  const width = () => page.$eval('.column', cell => cell.offsetWidth);
  const before = await width();
  await call('ResizableColumn', 'column');
  await drag('.column', 50);
  assert.equal(await width(), before + 50);
});

test('prompt', async () => {
  page.once('dialog', dialog => dialog.accept('Ana'));
  assert.equal(await call('Prompt', 'Name'), 'Ana');
  page.once('dialog', dialog => dialog.dismiss());
  assert.equal(await call('Prompt', 'Name'), '');
});

test('notification', async () => {
  await call('Notification', '<b>S</b>');
  const box = page.locator('.pelremex-notification.note');
  assert.equal(await box.textContent(), '<b>S</b>');
  assert.equal(await box.locator('i.icon, progress').count(), 2);
  await box.waitFor({ state: 'detached' });
});

test('clipboard', async () => {
  assert.equal(await call('CopyToClipboard', 'copied'), 'True');
  assert.equal(await page.evaluate(() => navigator.clipboard.readText()), 'copied');
});

test('idle timer', async () => {
  await call('IdleTimer', '500');
  assert.ok(await page.evaluate(() => localStorage.pelremex));
  await page.waitForSelector('#out:text-is("idle")');
});

test('download', async () => {
  const [download] = await Promise.all([page.waitForEvent('download'), call('SaveAs', 'data')]);
  assert.equal(download.suggestedFilename(), 'example.txt');
  assert.equal(require('node:fs').readFileSync(await download.path(), 'utf8'), 'data');
});

test('Quill', async () => {
  await call('LoadQuillContent', '{"ops":[{"insert":"A\\n"}]}');
  assert.equal(await call('GetText'), 'A\n');
  await call('LoadQuillHTMLContent', '<p><em>B</em></p>');
  assert.equal(await call('GetHTML'), '<p><em>B</em></p>');
  await call('InsertQuillText', 'C');
  assert.equal(await call('GetContent'), '{"ops":[{"attributes":{"italic":true},"insert":"CB"},{"insert":"\\n"}]}');
});
